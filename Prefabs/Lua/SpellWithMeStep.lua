-- Spell with me (one letter of a word): each subject's options show the word's letters, one the
-- asked one; a tapped letter is the answer, and a spelt word moves on.
function Init()
    WireOptions(function(picked, letter)
        self:ReceiveAnswer(picked, letter, nil)
    end)
end

function IntoScene()
    local letters = self.answerWordData.Data.KeyLetter
    for i = 0, self.optionButtons.Length - 1 do
        local option = self.optionButtons[i]
        option.gameObject:SetActive(i < letters.Length)
        if i < letters.Length then
            option:SetLetter(letters[i])
        end
    end
    OpenGuide()
end

function WordResult(right)
    self:SwitchReady()
end
